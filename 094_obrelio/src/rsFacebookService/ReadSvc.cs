/*
 * Reads a whole file through the file service and publishes it as one decoded string. Chunks of up
 * to 2046 bytes are read until the stream returns -1, and appendBytes adds only the bytes actually
 * read to a growing array. The result is decoded with the requested encoding, UTF-8 by default,
 * then set as data along with an audit record.
 */
using System;
using System.IO;

using mirorelCopyright;

using SupportClasses;

namespace rsFacebookService
{
	internal class ReadSvc : SvcBase
	{
		public string GetInfo()
		{
			string sInfo =  "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>"
						  + "<input name=file desc='The name of the file to read.' required=true/>"
						  + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
						  + "<output name=data desc='The file data.'/></mirorel:info>";
			return sInfo;
		}

		public void Execute( WebServiceContext context )
		{
			rsFile.FileInterfaceWriteable	file = (rsFile.FileInterfaceWriteable)context.GetService( "file.service" );

			string absolute;
			try
			{
				absolute = Utilities.GetOutputText( context.GetSourceValue( context.GetValue( "file" ) ), "utf-8" );
			}
			catch ( Exception e )
			{
				throw new WebServiceException("file:read", Utilities.ErrMsg( e ) );
			}

			string sContents    = "";
			string path			= null;
			string encoding     = null;

			try
			{
				path = file.GetRightPath( absolute );
				encoding = (context.GetValue("encoding") ?? "UTF-8").ToUpper();

				SupportStream fi = (SupportStream)file.Open( absolute, "r", false );

				int bytesRead;
				byte[] byteData = new byte[0];
				// The buffer is reused, so only its first bytesRead bytes are valid after each
				// Read, which is why appendBytes takes a size.
				byte[] byteRead = new byte[1023 * 2];

				while ( ( bytesRead = fi.Read(byteRead) ) > -1 )
				{
					byteData = appendBytes( byteData, byteRead, bytesRead);
				}
				sContents = Utilities.Encode( byteData, encoding );
				fi.Close();

			}
			catch ( IOException ioEx )
			{
				throw new WebServiceException("file:read", Utilities.ErrMsg( ioEx ) );
			}
			
			context.SetValue("data", sContents);
			context.AddAudit("File read.", "File data for " + path );
		}
		
		private byte[] appendBytes(byte[] Base, byte[] Arg , int size) 
		{
			// Returns a new array holding Base followed by the first size bytes of Arg; a size of
			// 0 returns a copy of Base.
			byte[] res = new byte[Base.Length + size];

			for(int i = 0 ; i < Base.Length ; i++)
				res[i] = Base[i];

			int j = 0;
			for(int i = Base.Length ; i < Base.Length + size; i++ , j++)
				res[i] = Arg[j];	


			return res;
		}
	}
}
