/*
 * Writes the data input to a file as bytes in the chosen encoding. Execute resolves the name
 * through sys.LF and turns mode and force into a flag string. It sends an error message to
 * OperationHelpers.b for an empty or "." path, then encodes the data, writes it through a handle
 * from FL and pushes the file name and a date.
 */
using System;
using System.IO;
namespace App.Web
{
	internal class WriteFileOperation : IOperation
	{
		/// <summary>
		/// Api description</summary>
		public string GetDescription()
		{
			string description = @"<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return description;
		}
		
		/// <summary>
		/// file:write
		/// Writes text data to a file in the given encoding, truncating or appending according to the mode.
		/// When force is set, missing folders are created.
		/// </summary>
		public void Execute(IOperationContext context)
		{
			
			IFileAccess sys = (FileService)context.Ls("file.service");
			
			//get parameters
			string fileName;
			try
			{
				fileName = OperationHelpers.o(context.LO(context.LR("file")), "utf-8");
			}
			catch(System.Exception e)
			{
				throw new ConnectorException("file:write", OperationHelpers.W(e));
			}
			
			string fullPath;
			try
			{
				fullPath = sys.LF(fileName);
			}
			catch(System.IO.IOException ioe)
			{
				throw new ConnectorException("file:write", OperationHelpers.W(ioe));
			}
			string mode = context.LR("mode");
			// A missing mode means truncate. A mode such as "replace" sets neither flag, so flags
			// stay "w" and trunca is false.
			if(mode == null)
			{
				mode = "truncate";
			}
			bool trunca = false;
			if(mode.Equals("truncate"))
			{
				trunca = true;
			}
			bool appe = (mode.Equals("append") ? true : false);
			bool force = BooleanParser.y(context.LR("force"));
			string data = context.LR("data");
			// A missing encoding defaults to UTF-8, and Encoding.GetEncoding matches names
			// regardless of case.
			string encoding = (context.LR("encoding") ?? "UTF-8").ToUpper();
			// Mode append with force true gives "w+f"; mode truncate with force false gives "w".
			string flags = "w";
			if(appe)
			{
				flags = flags + "+";
			}
			if(force)
			{
				flags = flags + "f";
			}
			if(fullPath == null || fullPath.Equals("") || fullPath.Equals("."))
			{
				OperationHelpers.b("The file name specified \"" + fullPath + "\" is not a valid file name.");
			}
			try
			{
				// Encoding happens before the file is opened, so an unknown encoding name or null
				// data throws an ArgumentException-family error before FL runs, and the
				// IOException handler does not catch it.
				byte[] contents = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				FileHandle file = (FileHandle)sys.FL(fileName, flags, trunca);
				file.LY(contents);
				file.LF();

			}
			catch(System.IO.IOException ioe)
			{
				OperationHelpers.J(ioe, "Unable to write data to \"" + fileName + "\". Error: " + OperationHelpers.W(ioe) + ".");
			}
			// The reported file is the name as given, not fullPath, and cdate comes from
			// OperationHelpers.J() at this point.
			context.Uc("file", fileName);
			context.Uc("cdate", OperationHelpers.J());
			context.UL("File write.", "File \"" + fileName + "\" was created on " + OperationHelpers.J() + ".");
		}
	}
}
