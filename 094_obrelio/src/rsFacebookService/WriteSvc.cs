/*
 * Writes a string to a file through the file service. The file input is resolved, the open flags
 * come from mode and force, and empty or "." paths are rejected. The data is encoded and written
 * in one call, then the file, a date and an audit record are reported.
 */
using System;
using System.Text;
using System.IO;

using mirorelCopyright;

using SupportClasses;

namespace rsFacebookService
{
	internal class WriteSvc : SvcBase
	{
		public string GetInfo()
		{
			string sInfo = "<mirorel:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=file desc='The name of the file.' required=true/>"
				+ "<input name=data desc='The data to be written to the file.' required=true/>"
				+ "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"
				+ "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>"
				+ "<output name=file desc='The full path of the file written to.'/>"
				+ "<output name=cdate desc='The modified date of the file.'/>"
				+ "</mirorel:info>";	
			
			return sInfo;
		}

		public void Execute( WebServiceContext context )
		{
			rsFile.FileInterfaceWriteable	file = (rsFile.FileInterfaceWriteable)context.GetService( "file.service" );

			string localpath;
			try
			{
				localpath = Utilities.GetOutputText( context.GetSourceValue( context.GetValue( "file" ) ), "utf-8" );
			}
			catch ( Exception e )
			{
				throw new WebServiceException("file:write", Utilities.ErrMsg( e ) );
			}

			string path;
			try
			{
				path = file.GetRightPath( localpath);
			}
			catch ( IOException ioEx )
			{
				throw new WebServiceException("file:write", Utilities.ErrMsg( ioEx ) );
			}
			
			// A missing mode means truncate; "truncate" sets trunc, "append" adds "+", and any
			// other value sets neither, which opens with "w" and trunc false.
			string mode = context.GetValue( "mode" );
			if ( mode == null )
				mode = "truncate";

			bool trunc = false;
			if ( mode.Equals( "truncate" ) )
				trunc = true;

			bool append = mode.Equals( "append" );
			bool force = PreProcessor.IsTrueOrYes( context.GetValue( "force" ) );

			string data = context.GetValue( "data" );
			string encoding = (context.GetValue("encoding") ?? "UTF-8").ToUpper();
			// The flags build up in order: append with force gives "w+f", and truncate without
			// force gives "w".
			string paramString = "w";

			if (append)
				paramString += "+";

			if (force)
				paramString += "f";

			// This check uses the path from GetRightPath, while opening and reporting use
			// localpath.
			if ( path == null || path.Equals( "" ) || path.Equals(".") )
			{
				Utilities.ThrowException( "The file name specified \"" + path + "\" is not a valid file name." );
			}

			try
			{
				// The data is encoded before the file is opened, so an unknown encoding name fails
				// in Encoding.GetEncoding without touching the file.
				byte[] byteData = System.Text.Encoding.GetEncoding( encoding ).GetBytes( data );
				SupportStream fi = (SupportStream)file.OpenWrite(localpath, paramString , trunc);
				fi.Write(byteData);
				fi.Close();
			}
			catch ( IOException ioEx )
			{
				Utilities.ThrowException( ioEx, "Unable to write data to \"" + localpath + "\". Error: " + Utilities.ErrMsg( ioEx ) + "." );
			}
			
			context.SetValue("file", localpath);
			context.SetValue("cdate", Utilities.GetDate());
			// Create a record of this occurance
			context.AddAudit("File write.", "File \"" + localpath + "\" was created on " + Utilities.GetDate() + "." );
		}

	}
}
