/*
 * Writes the "data" input to a file after encoding it, either truncating or appending. The path is
 * mapped, decoded and normalized. The normalized form is only used for validation, while filePath
 * is what gets opened and reported. The mode string passed to OpenFileForWrite is built from the
 * mode and force inputs.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cpo160t
{
	class INc : IExecuteWithLogging
	{
		public string GetSchemaXML()
		{
			string schema = "<rsb:info desc='Write encoded data to a file.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=file desc='The name of the file.' required=true/>"
				+ "<input name=data desc='The data to be written to the file.' required=true/>"
				+ "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"
				+ "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>"
				+ "<output name=file desc='The full path of the file written to.'/>"
				+ "<output name=cdate desc='The modified date of the file.'/>"
				+ "</rsb:info>";

			return schema;
		}

		public void ExecuteWithLogging(IRSBResult result)
		{
			IBasicFile newFileService =(BasicFileService)result.GetService("file.service");

			string filePath;

			try
			{
				filePath = RSBUtils.DecodeValue(result.MapPath(result.GetInputParam("file")), "utf-8");
			}
			catch (System.Exception e)
			{
				throw new RSBException("file:write", RSBUtils.GetErrMsg(e));
			}

			string normPath;

			try
			{
				normPath = newFileService.NormalizePath(filePath);
			}
			catch (System.IO.IOException e)
			{
				throw new RSBException("file:write", RSBUtils.GetErrMsg(e));
			}

			string mode = result.GetInputParam("mode");
			if (mode == null)
				mode = "truncate";

			// "truncate" gives writeMode true and mode "w", and "append" gives "w+". Any other
			// value gives writeMode false and no "+". force adds "f", so append with force becomes
			// "w+f".
			bool writeMode = false;
			if (mode.Equals("truncate"))
				writeMode = true;

			bool append = mode.Equals("append");

			bool force = ConvertUtils.ToBoolean(result.GetInputParam("force"));

			string data = result.GetInputParam("data");
			// The encoding name is uppercased and defaults to "UTF-8". An unknown name makes
			// Encoding.GetEncoding throw ArgumentException, which the IOException handler below
			// does not catch.
			string encoding = (result.GetInputParam("encoding") ?? "UTF-8").ToUpper();

			string m = "w";

			if (append)
				m = m + "+";

			if (force)
				m = m + "f";

			if (normPath == null || normPath.Equals("") || normPath.Equals("."))
				RSBUtils.ThrowException("The file name specified \"" + normPath + "\" is not a valid file name.");

			try
			{
				byte[] destArr = Encoding.GetEncoding(encoding).GetBytes(data);
				IBasicFileOutputStream output = (IBasicFileOutputStream)newFileService.OpenFileForWrite(filePath, m, writeMode);

				output.Write(destArr);
				output.CloseFile();
			}
			catch (System.IO.IOException e)
			{
				string msgStr = RSBUtils.GetErrMsg(e);
				RSBUtils.ThrowException(e, "Unable to write data to \"" + filePath + "\". Error: " + msgStr + ".");
			}

			result.SetOutputParam("file", filePath);
			// cdate is the time of this call from GetDateTime, not a date read from the file.
			result.SetOutputParam("cdate", RSBUtils.GetDateTime());

			result.SendResults("File write.", "File \"" + filePath + "\" was created on " + RSBUtils.GetDateTime() + ".");
		}
	}
}
