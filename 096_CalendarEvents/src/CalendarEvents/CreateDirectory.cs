/*
 * Creates a directory through the file service and reports its path and creation time. The path
 * input is resolved with kM and passed through FileHelper.x with "utf-8". It then goes to lC with
 * mode "f" when force is true, or "" otherwise.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Resources;

namespace CalendarEvents {
  internal class CreateDirectory : ICommand {
	public string Describe()
	{
		System.String s = "";
		s = s + "<rsb:info";
		s = s + " desc='Creates the directory specified by the path.'>";
		s = s + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
		s = s + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";
		s = s + "<input name=path desc='The path of the directory to be created.' required=true/>";
		s = s + "<output name=path desc='The directory created.'/>";
		s = s + "<output name=cdate desc='The create date of the directory.'/>";
		s = s + "</rsb:info>";
		return s;
	}

	public void Execute(ContactWriter a)
	{
		IFileService o = (IFileService)((FileServiceProvider) a.kR("file.service"));
		
		System.String d;
		try
		{
			d = FileHelper.x(a.kM(a.kJ("path")),"utf-8");
		}
		catch (System.Exception x)
		{
			// Any failure while resolving the path becomes a ServiceException tagged file:MakeDir.
			throw new ServiceException("file:MakeDir", FileHelper.u(x));
		}
		
		string str;
		str = "";
		bool x2 = ValueParser.ParseBool(a.kJ("force"));
		if (x2)
		{
			str = str + "f";
		}
		// A null or empty resolved path is passed to FileHelper.m before lC is tried.
		bool x3 = d == null || d.Equals("");
		if (x3)
		{
			FileHelper.m("Directory could not be created because invalid path was specified.");
		}
		try
		{
			o.lC(d,str);
		}
		catch (System.IO.IOException x4)
		{
			// An IOException from lC goes to FileHelper.m, together with the path and
			// FileHelper.u's text for the error.
			FileHelper.m("Unable to create directory to \"" + d + "\". Error: " + FileHelper.u(x4) + ".");
		}
		
		a.tD("path", d);
		a.tD("cdate", FileHelper.c());
		a.tY("Directory creation.", "Directory \"" + d + "\" was created on " + FileHelper.c() + ".");
	}
  }


}
