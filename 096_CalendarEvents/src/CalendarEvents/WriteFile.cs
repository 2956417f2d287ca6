/*
 * Writes the data input to a file in the requested encoding and reports the path and a date.
 * Execute resolves the path and takes aI's value for it. It then builds a mode string from the
 * mode and force inputs, opens the stream with hY, and writes all the bytes in one call.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Text;
using System.Resources;

namespace CalendarEvents {
  internal class WriteFile : ICommand {
	public string Describe()
	{
		System.String s = "";
		s = s + "<rsb:info";
		s = s + " desc='Write encoded data to a file.'>";
		s = s + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
		s = s + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";
		s = s + "<input name=file desc='The name of the file.' required=true/>";
		s = s + "<input name=data desc='The data to be written to the file.' required=true/>";
		s = s + "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>";
		s = s + "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>";
		s = s + "<output name=file desc='The full path of the file written to.'/>";
		s = s + "<output name=cdate desc='The modified date of the file.'/>";
		s = s + "</rsb:info>";
		return s;
	}

	public void Execute(ContactWriter a)
	{
		IFileReader o = (IFileReader) ((FileServiceProvider) a.kR("file.service"));
		
		System.String d;
		try
		{
			d = FileHelper.x(a.kM(a.kJ("file")), "utf-8");
		}
		catch (System.Exception x)
		{
			throw new ServiceException("file:write", FileHelper.u(x));
		}
		
		string str;
		try
		{
			str = o.aI(d);
		}
		catch (System.IO.IOException x)
		{
			throw new ServiceException("file:write", FileHelper.u(x));
		}
		
		string str2;
		str2 = a.kJ("mode");
		// A missing mode is treated as truncate.
		if (str2 == null)
		{
			str2 = "truncate";
		}
		bool flag;
		flag = false;
		// flag is true only for the exact text "truncate", and flag2 only for "append". Any other
		// spelling leaves both false, so the mode string stays "w" and hY gets false.
		bool x2 = str2.Equals("truncate");
		if (x2)
		{
			flag = true;
		}
		
		bool flag2;
		flag2 = str2.Equals("append");
		bool flag3;
		flag3 = ValueParser.ParseBool(a.kJ("force"));
		string text;
		text = a.kJ("data");
		System.String w;
		System.String str3;
		w = (a.kJ("encoding") ?? "UTF-8").ToUpper();
		// The mode string starts as "w", gains "+" for append and "f" for force. Append with force
		// gives "w+f", and truncate without force gives "w".
		str3 = "w";
		if (flag2)
		{
			str3 = str3 + "+";
		}
		
		if (flag3)
		{
			str3 = str3 + "f";
		}
		
		// A value from aI that is null, empty or "." goes to FileHelper.m before anything is
		// written.
		bool x3 = str == null || str.Equals("") || str.Equals(".");
		if (x3)
		{
			FileHelper.m("The file name specified \"" + str + "\" is not a valid file name.");
		}
		try
		{
			// The text is encoded before hY opens the stream. An unknown encoding name throws from
			// Encoding.GetEncoding before the file is touched, and that exception is not an
			// IOException, so the catch below does not handle it.
			byte[] bytes = System.Text.Encoding.GetEncoding(w).GetBytes(text);
			FileStream stream = (FileStream) (o.hY(d, str3, flag));
			stream.kv(bytes);
			stream.kD();
		}
		catch (System.IO.IOException x4)
		{
			FileHelper.p(x4, "Unable to write data to \"" + d + "\". Error: " + FileHelper.u(x4) + ".");
		}
		
		a.tD("file", d);
		a.tD("cdate", FileHelper.c());
		a.tY("File write.", "File \"" + d + "\" was created on " + FileHelper.c() + ".");
	}
  }


}
