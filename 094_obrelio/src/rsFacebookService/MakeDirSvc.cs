/*
 * Creates a directory through the file service for a web-service call. The path input is resolved
 * to text, the force input becomes the "f" flag for MakeDir, and an empty path is rejected; on
 * success the path, a creation date and an audit record are written to the context.
 */
using System;
using System.IO;

using mirorelCopyright;

using SupportClasses;

namespace rsFacebookService
{
	internal class MakeDirSvc : SvcBase
	{
		public string GetInfo()
		{
			string sInfo = "<mirorel:info desc='Creates the directory specified by the path.'>" 
				+ "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=path desc='The path of the directory to be created.' required=true/>"
				+ "<output name=path desc='The directory created.'/>"
				+ "<output name=cdate desc='The create date of the directory.'/>"
				+ "</mirorel:info>";

			return sInfo;
		}
		public void Execute( WebServiceContext context )
		{
			rsFile.FileInterfaceWriteable	file = (rsFile.FileInterfaceWriteable)context.GetService( "file.service" );

			string path;
			try
			{
				path = Utilities.GetOutputText( context.GetSourceValue( context.GetValue( "path" ) ), "utf-8" );
			}
			catch ( Exception e )
			{
				throw new WebServiceException("file:MakeDir", Utilities.ErrMsg( e ) );
			}

			string paramString = "";

			// With force set, the flag string is "f", the same flag the other services here pass
			// to MakeDir; otherwise the flag string is empty.
			bool force = PreProcessor.IsTrueOrYes( context.GetValue( "force" ) );

			if (force)
				paramString += "f";
			
			if (path == null || path.Equals(""))
			{
				Utilities.ThrowException("Directory could not be created because invalid path was specified.");
			}

			try
			{
				file.MakeDir( path, paramString );
			}
			catch ( IOException ioEx )
			{
				// IO failures are rethrown with the path and the file service's message.
				string ex = Utilities.ErrMsg( ioEx );
				Utilities.ThrowException( "Unable to create directory to \"" + path + "\". Error: " + ex + "." );
			}

			context.SetValue("path", path);
			// cdate comes from Utilities.GetDate at this moment, not from the file system.
			context.SetValue("cdate", Utilities.GetDate());

			// Create a record of this occurance
			context.AddAudit("Directory creation.", "Directory \"" + path + "\" was created on " + Utilities.GetDate() + ".");
		}
	}
}
