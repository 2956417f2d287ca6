/*
 * Writes the "data" text to a file. Execute decodes the path, asks the file service for the file
 * name, and builds a write-mode string from the mode and force inputs. It rejects a null, empty or
 * "." name, encodes the data with the requested encoding and writes it in one call through the
 * stream returned by OpenWrite. It then outputs the path, with the current time as cdate.
 */
using System;
using System.IO;
using System.Text;

namespace QueryEngine
{
	///<summary>Writes text data to a file.</summary>
    internal class WriteFile : IValueReader
	{
		public string GetDescription()
		{

			string method = 	"<rsb:info desc='Write encoded data to a file.'>" + 
								"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
								"<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
								"<input name=file desc='The name of the file.' required=true/>" +
								"<input name=data desc='The data to be written to the file.' required=true/>" +
								"<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" +
								"<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" +
								"<output name=file desc='The full path of the file written to.'/>" +
								"<output name=cdate desc='The modified date of the file.'/>" +
							"</rsb:info>";

			return method;
		}

		public void Execute(IHostContext settings)
		{
			IFileSystem fileService = (FileServiceProvider)settings.GetObject("file.service");

			string path;
			try
			{
				path = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new MetadataException("file:write", OperationHelpers.ExceptionMessage(e));
			}

			string fileName;
			try
			{
				fileName = fileService.GetFileName(path);
			}
			catch (IOException e)
			{
				throw new MetadataException("file:write", OperationHelpers.ExceptionMessage(e));
			}

			// A missing mode means truncate. The values are compared exactly, so any other text
			// leaves both truncate and append false.
			string mode = settings.GetText("mode");

			if (mode == null)
			{
				mode = "truncate";
			}

			bool truncate = false;
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}

			bool append = (mode.Equals("append")) ? true : false;

			bool force = ValueParser.ParseBool(settings.GetText("force"));

			string data = settings.GetText("data");
			string encoding = (settings.GetText("encoding") ?? "UTF-8").ToUpper();

			// The mode string starts as "w", gains "+" for append and then "f" for force; append
			// with force gives "w+f".
			string writeMode = "w";
			if (append) 
			{ 
				writeMode += "+"; 
			}

			if (force)
			{
				writeMode += "f";
			}

			// A null, empty or "." file name is refused before any bytes are encoded or written.
			if (fileName == null || fileName.Equals("") || fileName.Equals(".")) {
				OperationHelpers.Error("The file name specified \"" + fileName + "\" is not a valid file name.");
			}

			try
			{
				// The data is encoded before the file is opened, so an unknown encoding name fails
				// before the file is touched.
				byte[] input = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				// truncate is passed separately from the mode string, so "w" alone does not decide
				// whether existing content is cleared.
				IFileStream fileWriter = (IFileStream) fileService.OpenWrite(path, writeMode, truncate);
				fileWriter.Write(input);
				fileWriter.Close();
			}
			catch (IOException e)
			{
				OperationHelpers.Error(e, "Unable to write data to \"" + path + "\". Error: " + OperationHelpers.ExceptionMessage(e) + ".");
			}

			settings.SetText("file", path);
			settings.SetText("cdate", OperationHelpers.GetNowTimestampString());
			settings.AddText("File write.", "File \"" + path + "\" was created on " + OperationHelpers.GetNowTimestampString() + ".");
		}

	}
}
