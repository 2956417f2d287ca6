/*
 * Creates a directory from the "path" input. Execute decodes the path as UTF-8, turns the force
 * input into the mode string "f" or an empty mode, rejects a null or empty path, and calls the
 * file service's Move with that path and mode. On success it outputs the path and the current
 * timestamp as cdate.
 */
using System;
using System.IO;

namespace QueryEngine
{
	///<summary>Creates the specified directory, and all required directories along the way.</summary>
    internal class MakeDirectory : IValueReader
	{
		public string GetDescription()
		{

			string method = 	"<rsb:info desc='Creates the directory specified by the path.'>" + 
								"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
								"<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
								"<input name=path desc='The path of the directory to be created.' required=true/>" +
								"<output name=path desc='The directory created.'/>" +
								"<output name=cdate desc='The create date of the directory.'/>" +
							"</rsb:info>";

			return method;
		}

		public void Execute(IHostContext settings)
		{
			IRemoteFileSystem fileService = (FileServiceProvider)settings.GetObject("file.service");


			string path;
			try
			{
				path = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("path")), "utf-8");
			}
			catch (Exception e)
			{
				throw new MetadataException("file:MakeDir", OperationHelpers.ExceptionMessage(e));
			}

			string mode = "";
			// force decides whether mode carries "f", which the description ties to creating
			// missing parent directories.
			bool force = ValueParser.ParseBool(settings.GetText("force"));

			if (force) mode += "f";

			// The check runs after decoding, so an input that decodes to an empty string is also
			// rejected.
			if (path == null || path.Equals("")) OperationHelpers.Error("Directory could not be created because invalid path was specified.");

			try
			{
				// Move is the file service call used here to create the directory, and the mode
				// string is passed through as it is.
				fileService.Move(path, mode);
			}
			catch (IOException e)
			{
				string msg = OperationHelpers.ExceptionMessage(e);
				OperationHelpers.Error("Unable to create directory to \"" + path + "\". Error: " + msg + ".");
			}

			settings.SetText("path", path);
			// cdate and the message each call GetNowTimestampString separately, so the two
			// timestamps can differ slightly.
			settings.SetText("cdate", OperationHelpers.GetNowTimestampString());
			settings.AddText("Directory creation.", "Directory \"" + path + "\" was created on " + OperationHelpers.GetNowTimestampString() + ".");
		}
	}
}
