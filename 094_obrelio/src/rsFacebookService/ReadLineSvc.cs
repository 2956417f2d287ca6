/*
 * Reads a text file one byte at a time and publishes it as numbered records split on a separator.
 * Each byte is appended to a buffer, and equals checks whether the buffer now ends with the
 * separator's bytes in the chosen encoding. On a match, subArray cuts off the bytes before the
 * separator, which are published with the line number and an audit. Whatever is left at the end of
 * the file becomes the last record.
 */
using System;
using System.Text;
using System.IO;

using mirorelCopyright;

using SupportClasses;

namespace rsFacebookService
{
	internal class ReadLineSvc : SvcBase
	{
		public string GetInfo()
		{
			string sInfo =  "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>"
						  + "<input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' />"
						  + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
						  + "<output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></mirorel:info>";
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
				throw new WebServiceException("file:readLine", Utilities.ErrMsg( e ) );
			}

			string path			= null;
			string separator	= "\n";

			SupportStream fi = null;

			string encoding     = "";
			try
			{
				path = file.GetRightPath( absolute );
				fi = (SupportStream)file.Open(absolute, "r", false);
				separator = context.GetValue( "separator" );
				// A missing encoding defaults to "UTF-8"; the uppercased name encodes both the
				// data and the separator.
				encoding= (context.GetValue( "encoding" ) ?? "UTF-8").ToUpper();
				
				int bytesRead;
				int l             = 1;
				byte[] byteRead   = new byte[1];
				byte[] linef      = new byte[0];

				//read
				while ( ( bytesRead = fi.Read(byteRead) ) != -1 )
				{				
					//parse
					linef = agregar(linef , byteRead);
					int indice = equals(linef ,separator, encoding);
					if (indice != -1){
						//write the result
						context.SetValue("data",Utilities.Encode(subArray(linef,indice), encoding));
						context.SetValue("line",l + "");
						context.AddAudit("File read.", "File data for " + path );
						linef = new byte[0];
						l++;
					}
				
				}
				// Nulling the stream after closing it keeps the finally block from closing it a
				// second time.
				fi.Close();
				fi = null;

				//write the result
				context.SetValue("data",Utilities.Encode(linef, encoding));
				context.SetValue("line",l + "");
				context.AddAudit("File read.", "File data for " + path );

			}
			catch ( IOException ioEx )
			{
				throw new WebServiceException("file:read", Utilities.ErrMsg( ioEx ) );
			}
			finally
			{
				if (fi != null)
				{
					fi.Close();
				}
			}
		}

		/// <summary>
		/// Find if a bigger array ends with an equal array 
		/// </summary>
		/// <param name="data">Bigger array</param>
		/// <param name="cmp">Equal array</param>
		/// <param name="encoding">Encoding of the file, used for the separator too</param>
		/// <returns>If the search is successfull it returns the length of the data before the equal array, but if it is unsuccesfull it returns -1</returns>
		private int equals(byte[] data , string cmp, string encoding){
			// Walks the separator and the data backwards from their ends and returns where the
			// separator starts, or -1 on a mismatch or when the data is shorter. Example: "ab\r\n"
			// with "\r\n" gives 2. An empty separator matches at data.Length, so every byte
			// becomes its own record.
			Encoding enc = Encoding.GetEncoding(encoding);
			byte[] cmb = enc.GetBytes(cmp);
			int i = -1 , j = 0;
			i = cmb.Length - 1;
			j = data.Length - 1;
			while (i >= 0  && j >= 0) 
			{
				if (cmb[i] != data[j])
				{
					return -1;	
				}
				i--;
				j--;
			}
			if (i == -1)
			{
				return j + 1;
			}
			else if (j != -1)
			{
				return -1;
			}
			return -1;
		}
		/// <summary>
		/// Agregate two arrays
		/// </summary>
		/// <param name="Base">First Array</param>
		/// <param name="Arg">Second Array</param>
		/// <returns>The two arrays joined</returns>
		private byte[] agregar(byte[] Base, byte[] Arg) 
		{
			byte[] res = new byte[Base.Length + Arg.Length];

			for(int i = 0 ; i < Base.Length ; i++)
				res[i] = Base[i];

			for(int i = Base.Length ; i < res.Length ; i++)
				res[i] = Arg[i - Base.Length];	

			return res;
		}
		/// <summary>
		/// Gets a subarray from a bigger array
		/// </summary>
		/// <param name="Base">Bigger array</param>
		/// <param name="Arg">Number of elements to get</param>
		/// <returns>The subArray</returns>
		private byte[] subArray(byte[] Base, int Arg) 
		{
			// Copies the first Arg bytes; the index from equals never exceeds the buffer length.
			byte[] res = new byte[Arg];

			for(int i = 0 ; i < res.Length ; i++)
				res[i] = Base[i];

			return res;
		}
	}
}
