/*
 * Creates one directory through the file service taken from the context, then outputs the path and
 * a creation date and logs a message. The path input passes through sA and then ConnectorHelpers.T
 * with "utf-8". Any failure there is rethrown as a ConnectorException tagged "file:MakeDir".
 */
using System;
namespace App.Labels
{
	internal class CreateDirectoryCommand : ICommandDefinition
	{
		public string Describe()
		{
			string info = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return info;
		}
		public void Execute(ConnectorContext context)
		{
			IFileService fileService = (FileSystemService)context.sz("file.service");
			string path;
			try
			{
				path = ConnectorHelpers.T(context.sA(context.sr("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new ConnectorException("file:MakeDir", ConnectorHelpers.c(ex));
			}
			// Ft receives an empty flag string unless the force input converts to true, in which
			// case it receives "f".
			string flags = "";
			bool force = ConversionHelpers.l(context.sr("force"));
			if (force)
			{
				flags += "f";
			}
			if (path == null || path.Equals(""))
			{
				ConnectorHelpers.l("Directory could not be created because invalid path was specified.");
			}
			string[] message;
			try
			{
				// An IOException from Ft is reported through ConnectorHelpers.l with the path and
				// error text. The outputs below are still written if that call returns.
				fileService.Ft(path, flags);
			}
			catch (System.IO.IOException ex)
			{
				string error = ConnectorHelpers.c(ex);
				message = new string[5];
				message[0] = "Unable to create directory to \"";
				message[1] = path;
				message[2] = "\". Error: ";
				message[3] = error;
				message[4] = ".";
				ConnectorHelpers.l(string.Concat(message));
			}
			context.vs("path", path);
			// cdate and the message each take their date from a separate ConnectorHelpers.c()
			// call.
			context.vs("cdate", ConnectorHelpers.c());
			message = new string[5];
			message[0] = "Directory \"";
			message[1] = path;
			message[2] = "\" was created on ";
			message[3] = ConnectorHelpers.c();
			message[4] = ".";
			context.vo("Directory creation.", string.Concat(message));
		}
	}
}
