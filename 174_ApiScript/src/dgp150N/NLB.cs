/*
 * Writes the data input to a file in a chosen encoding and reports the path written. Yb resolves
 * the file input to a path, turns the mode and force inputs into an open-mode string, encodes the
 * data, writes it through the writer the file service returns and then closes it. Exceptions while
 * resolving the path are rethrown as NaQ errors tagged file:write. On success it pushes the path
 * and a cdate as outputs and emits one record describing the write.
 */
using System;
using System.IO;
using System.Text;

namespace dgp150N
{
	internal class NLB : dgp129N.CW
	{
		public string cq()
		{
			string text = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return text;
		}

		public void Yb(dgp134N.NaF context)
		{
			dgp129N.NrC fileService = (dgp129N.NrL)context.gT("file.service");
			string path;
			try
			{
				// The input lookup and the decode are both inside the try, so an exception from
				// either one is rewrapped as an NaQ with the file:write tag.
				path = dgp129N.NLW.J(context.gf(context.gK("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new dgp129N.NaQ("file:write", dgp129N.NLW.F(ex));
			}
			string fileName;
			try
			{
				fileName = fileService.RE(path);
			}
			catch (IOException ex2)
			{
				throw new dgp129N.NaQ("file:write", dgp129N.NLW.F(ex2));
			}
			string mode = context.gK("mode");
			bool flag = mode == null;
			if (flag)
			{
				mode = "truncate";
			}
			// truncate is true only for mode "truncate". An unknown mode passes false.
			bool truncate = false;
			bool flag3 = mode.Equals("truncate");
			if (flag3)
			{
				truncate = true;
			}
			bool append = mode.Equals("append");
			bool force = dgp129N.NPF.C(context.gK("force"));
			string data = context.gK("data");
			// A missing encoding falls back to UTF-8, and the name is upper-cased before
			// Encoding.GetEncoding looks it up.
			string encoding = (context.gK("encoding") ?? "UTF-8").ToUpper();
			// openMode starts as w, gains + for append and f for force. For example, append with
			// force gives w+f, and truncate without force gives w.
			string openMode = "w";
			bool flag6 = append;
			if (flag6)
			{
				openMode += "+";
			}
			bool flag7 = force;
			if (flag7)
			{
				openMode += "f";
			}
			bool flag8 = fileName == null || fileName.Equals("") || fileName.Equals(".");
			if (flag8)
			{
				dgp129N.NLW.C("The file name specified \"" + fileName + "\" is not a valid file name.");
			}
			try
			{
				// Encoding.GetEncoding throws ArgumentException for an unknown name, and the
				// IOException handler below does not catch that.
				byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				// The truncate flag is passed alongside openMode, so truncation is signalled
				// separately from the + letter that append adds.
				dgp129N.Nkd writer = (dgp129N.Nkd)fileService.q(path, openMode, truncate);
				writer.gL(bytes);
				writer.Rq();
			}
			catch (IOException ex3)
			{
				dgp129N.NLW.m(ex3, "Unable to write data to \"" + path + "\". Error: " + dgp129N.NLW.F(ex3) + ".");
			}
			context.cP("file", path);
			context.cP("cdate", dgp129N.NLW.N());
			dgp134N.NaF naF = context;
			string title = "File write.";
			string[] array = new string[5];
			array[0] = "File \"";
			array[1] = path;
			array[2] = "\" was created on ";
			array[3] = dgp129N.NLW.N();
			array[4] = ".";
			naF.cn(title, string.Concat(array));
		}
	}
}
