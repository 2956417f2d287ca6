/*
 * Creates a directory through the file service and outputs its path and a creation time. A true
 * force input adds "f" to the mode string passed to pQ.
 */
using System;
using System.IO;

namespace OfxRequests
{
    /// <summary>
    /// Mkdir.
    /// </summary>
	class MakeDirOperation: IProcedure
    {
        /// <summary>
        /// Root tag of MakeDir.
        /// </summary>
        /// <returns>The info.</returns>
        public virtual string DescribeXml()
		{
			string s = "<rsb:info desc='Creates the directory specified by the path.'>" +
					   "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
					   "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
					   "<input name=path desc='The path of the directory to be created.' required=true/>" +
					   "<output name=path desc='The directory created.'/>" +
					   "<output name=cdate desc='The create date of the directory.'/>" +
					   "</rsb:info>";

			return s;
		}

        /// <summary>
        /// For MakeDir.
        /// </summary>
        public virtual void Run(ProcedureContext context)
		{
			IFileService fileServ = (FileServiceClient)context.JD("file.service");

			string strDir;
			// Stays "" unless force is true, in which case it becomes "f".
			string strMode = "";
			bool blForce;

			try
			{
				strDir = OperationHelper.H(context.Jb(context.JK("path")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OfxException("file:MakeDir", OperationHelper.j(e));
			}

			blForce = NumberUtil.R(context.JK("force"));
			if (blForce)
			{
				strMode += "f";
			}

			// Checked after OperationHelper.H has decoded the resolved path.
			if ((strDir == null) || (strDir.Equals("")))
			{
				OperationHelper.c("Directory could not be created because invalid path was specified.");
			}

			try
			{
				fileServ.pQ(strDir, strMode);
			}
			catch (IOException e)
			{
				String strMesg = OperationHelper.j(e);
				OperationHelper.c("Unable to create directory to \"" + strDir + "\". Error: " + strMesg + ".");
			}

			context.hi("path", strDir);
			context.hi("cdate", OperationHelper.M());
			context.ht("Directory creation.", "Directory \"" + strDir + "\" was created on " + OperationHelper.M() + ".");
		}
    }
}
