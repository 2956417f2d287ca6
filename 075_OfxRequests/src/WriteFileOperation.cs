/*
 * Encodes the data input with the chosen encoding and writes it to a file opened through the file
 * service. The open mode string is built from the mode and force inputs. The operation then
 * outputs the path and a time. Path-decoding failures become OfxException tagged "file:write", and
 * write-time IOException is reported through OperationHelper.M.
 */
using System;		 // for Exception
using System.IO;

namespace OfxRequests
{
    /// <summary>
    /// Write.
    /// </summary>
	class WriteFileOperation: IProcedure
    {
        /// <summary>
        /// Root tag of Write_Regular_File.
        /// </summary>
        /// <returns>The info.</returns>
        public virtual string DescribeXml()
		{
			string s = "<rsb:info desc='Write encoded data to a file.'>" +
					   "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
					   "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
					   "<input name=file desc='The name of the file.' required=true/>" +
					   "<input name=data desc='The data to be written to the file.' required=true/>" +
					   "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" +
					   "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" +
					   "<output name=file desc='The full path of the file written to.'/>" +
					   "<output name=cdate desc='The modified date of the file.'/>" +
					   "</rsb:info>";

			return s;
		}

        /// <summary>
        /// For Write_Regular_File.
        /// </summary>
        public virtual void Run(ProcedureContext context)
		{
			IExtendedFileService fileServ = (FileServiceClient)context.JD("file.service");

			string strFile;

			try
			{
				strFile = OperationHelper.H(context.Jb(context.JK("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OfxException("file:write", OperationHelper.j(e));
			}

			string strFile2;

			try
			{
				// This result is used only in the name check below. rh and the outputs use
				// strFile.
				strFile2 = fileServ.xU(strFile);
			}
			catch (IOException e)
			{
				throw new OfxException("file:write", OperationHelper.j(e));
			}

			// A missing mode means truncate. Any value other than truncate or append leaves both
			// flags false, which opens with "w" and truncate false.
			string strMode = context.JK("mode");
			if (strMode == null)
				strMode = "truncate";
			bool blTruncate = false;

			if (strMode.Equals("truncate"))
				blTruncate = true;

			bool blAppend = strMode.Equals("append");

			bool blForce = NumberUtil.R(context.JK("force"));

			string strData = context.JK("data");

			string strEncoding = (context.JK("encoding") ?? "UTF-8").ToUpper();

			// Example: append with force gives "w+f", and truncate without force gives "w".
			string mode = "w";

			if (blAppend)
				mode += "+";
			if (blForce)
				mode += "f";

			// Rejects a null or empty resolved name and the bare name ".".
			if ((strFile2 == null) || (strFile2.Equals("")) || (strFile2.Equals(".")))
			{
				OperationHelper.c("The file name specified \"" + strFile2 + "\" is not a valid file name.");
			}

			try
			{
				// Encoding.GetEncoding throws ArgumentException, not IOException, for an unknown
				// name, so that case is not caught here.
				byte[] bt2write = System.Text.Encoding.GetEncoding(strEncoding).GetBytes(strData);

				ByteStream f = (ByteStream)fileServ.rh(strFile, mode, blTruncate);
				f.JV(bt2write);

				f.Jr();
			}
			catch (IOException e)
			{
				// Only IOException is reported here. Other exceptions pass through, and in that
				// case no output row is written.
				OperationHelper.M(e, "Unable to write data to \"" + strFile + "\". Error: " + OperationHelper.j(e) + ".");
			}

			context.hi("file", strFile);
			context.hi("cdate", OperationHelper.M());
			context.ht("File write.", "File \"" + strFile + "\" was created on " + OperationHelper.M() + ".");
		}
    }
}
