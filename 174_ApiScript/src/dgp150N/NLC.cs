/*
 * Creates a directory from the path input and reports it. Yb resolves the path, builds a flags
 * string, checks for an empty path, calls the file service's au with the path and flags, and then
 * pushes the path and a cdate with one record. Exceptions while resolving the path become NaQ
 * errors tagged file:MakeDir.
 */
using System;
using System.IO;

namespace dgp150N
{
	internal class NLC : dgp129N.CW
	{
		public string cq()
		{
			string text = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return text;
		}

		public void Yb(dgp134N.NaF context)
		{
			dgp129N.NrH fileService = (dgp129N.NrL)context.gT("file.service");
			string path;
			try
			{
				path = dgp129N.NLW.J(context.gf(context.gK("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new dgp129N.NaQ("file:MakeDir", dgp129N.NLW.F(ex));
			}
			// flags is either empty or f, where f comes from a true force input and is passed
			// straight to au.
			string flags = "";
			bool flag = dgp129N.NPF.C(context.gK("force"));
			if (flag)
			{
				flags += "f";
			}
			// The empty check runs on the resolved path, after decoding, not on the raw input.
			flag = (path == null || path.Equals(""));
			if (flag)
			{
				dgp129N.NLW.C("Directory could not be created because invalid path was specified.");
			}
			try
			{
				fileService.au(path, flags);
			}
			catch (IOException ex2)
			{
				string str = dgp129N.NLW.F(ex2);
				// An IOException from au is reported through NLW.C with the path and the error
				// text.
				dgp129N.NLW.C("Unable to create directory to \"" + path + "\". Error: " + str + ".");
			}
			context.cP("path", path);
			context.cP("cdate", dgp129N.NLW.N());
			dgp134N.NaF naF = context;
			string title = "Directory creation.";
			string[] array = new string[5];
			array[0] = "Directory \"";
			array[1] = path;
			array[2] = "\" was created on ";
			array[3] = dgp129N.NLW.N();
			array[4] = ".";
			naF.cn(title, string.Concat(array));
		}
	}
}
