/*
 * Creates one directory for the request. The path input goes through context.pf and
 * OperationHelper.D, and the force flag becomes the option string for fileService.Wg. On success,
 * a row with path and cdate is written to the context. A failure while reading the path becomes
 * MarketoException2 with code file:MakeDir. An IOException from Wg is reported through
 * OperationHelper.G with the path and the error text.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class CreateDirectoryOperation : ConnectorBase
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			IFileService fileService = (FileService)context.pl("file.service");
			string path;
			try
			{
				path = OperationHelper.D(context.pf(context.pJ("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new MarketoException2("file:MakeDir", OperationHelper.e(ex));
			}
			// options stays "" when force is false and becomes "f" when it is true.
			string options = "";
			bool force = ValueConverter.b(context.pJ("force"));
			if (force)
			{
				options += "f";
			}
			if (path == null || path.Equals(""))
			{
				OperationHelper.G("Directory could not be created because invalid path was specified.");
			}
			try
			{
				fileService.Wg(path, options);
			}
			catch (IOException ex)
			{
				string message = OperationHelper.e(ex);
				OperationHelper.G(string.Concat(new string[]
				{
					"Unable to create directory to \"",
					path,
					"\". Error: ",
					message,
					"."
				}));
			}
			context.Sm("path", path);
			context.Sm("cdate", OperationHelper.F());
			context.So("Directory creation.", string.Concat(new string[]
			{
				"Directory \"",
				path,
				"\" was created on ",
				OperationHelper.F(),
				"."
			}));
		}
	}
}
