/*
 * Creates the directory at the mapped, decoded "path" input, adding "f" to the mode when force is
 * set, and reports the path and the current time.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cpo160t
{
	class INu : IExecuteWithLogging
	{
		public string GetSchemaXML()
		{
			string schema = "<rsb:info desc='Creates the directory specified by the path.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=path desc='The path of the directory to be created.' required=true/>"
				+ "<output name=path desc='The directory created.'/>"
				+ "<output name=cdate desc='The create date of the directory.'/>"
				+ "</rsb:info>";

			return schema;
		}

		public void ExecuteWithLogging(IRSBResult result)
		{
			IBasicFileService newFileService = (BasicFileService)result.GetService("file.service");

			string dirPath;

			try
			{
				dirPath = RSBUtils.DecodeValue(result.MapPath(result.GetInputParam("path")), "utf-8");
			}
			catch (System.Exception e)
			{
				throw new RSBException("file:MakeDir", RSBUtils.GetErrMsg(e));
			}

			string mode = "";

			bool force = ConvertUtils.ToBoolean(result.GetInputParam("force"));
			if (force)
				mode += "f";

			// A path that decodes to empty is rejected before the file service is called.
			if (dirPath == null || dirPath.Equals(""))
				RSBUtils.ThrowException("Directory could not be created because invalid path was specified.");

			try
			{
				newFileService.CreateDir(dirPath, mode);
			}
			catch (System.IO.IOException e)
			{
				string msgStr = RSBUtils.GetErrMsg(e);

				// The IOException's message goes into the new error text, but the exception object
				// itself is not passed on.
				RSBUtils.ThrowException("Unable to create directory to \"" + dirPath + "\". Error: " + msgStr + ".");
			}

			result.SetOutputParam("path", dirPath);
			// cdate is the time of this call, not a date read from the directory.
			result.SetOutputParam("cdate", RSBUtils.GetDateTime());

			result.SendResults("Directory creation.", "Directory \"" + dirPath + "\" was created on " + RSBUtils.GetDateTime() + ".");
		}
	}
}
