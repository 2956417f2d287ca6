/*
 * Writes the data input to a file in one call. The mode, force and encoding inputs become an
 * option string and a truncate flag for fileAccess.Cm. The data is encoded with
 * System.Text.Encoding under the upper-cased encoding name, and the bytes go out through
 * handle.pU. Failures while reading the path or calling pC on it become MarketoException2 with
 * code file:write. On success, a row with the file path and cdate is written.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class WriteFileOperation : ConnectorBase
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			IFileAccess fileAccess = (FileService)context.pl("file.service");
			string path;
			try
			{
				path = OperationHelper.D(context.pf(context.pJ("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new MarketoException2("file:write", OperationHelper.e(ex));
			}
			string name;
			try
			{
				name = fileAccess.pC(path);
			}
			catch (IOException ex)
			{
				throw new MarketoException2("file:write", OperationHelper.e(ex));
			}
			string mode = context.pJ("mode");
			if (mode == null)
			{
				mode = "truncate";
			}
			bool truncate = false;
			// Only an exact "truncate" sets the truncate flag. An unknown mode leaves truncate and
			// append false.
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}
			bool append = mode.Equals("append");
			bool force = ValueConverter.b(context.pJ("force"));
			string data = context.pJ("data");
			string encoding = (context.pJ("encoding") ?? "UTF-8").ToUpper();
			// Option letters are concatenated. Mode append with force true gives "w+f" with
			// truncate false, while mode truncate with force false gives "w" with truncate true.
			string options = "w";
			if (append)
			{
				options += "+";
			}
			if (force)
			{
				options += "f";
			}
			// The check runs after the options are built, and it uses the name from fileAccess.pC
			// rather than the raw input.
			if (name == null || name.Equals("") || name.Equals("."))
			{
				OperationHelper.G("The file name specified \"" + name + "\" is not a valid file name.");
			}
			try
			{
				// Encoding.GetEncoding throws for a name it does not recognise. That exception is
				// not an IOException, so the catch below does not handle it.
				byte[] bytes = Encoding.GetEncoding(encoding).GetBytes(data);
				FileHandle handle = (FileHandle)fileAccess.Cm(path, options, truncate);
				handle.pU(bytes);
				handle.pC();
			}
			catch (IOException ex)
			{
				OperationHelper.b(ex, string.Concat(new string[]
				{
					"Unable to write data to \"",
					path,
					"\". Error: ",
					OperationHelper.e(ex),
					"."
				}));
			}
			context.Sm("file", path);
			context.Sm("cdate", OperationHelper.F());
			context.So("File write.", string.Concat(new string[]
			{
				"File \"",
				path,
				"\" was created on ",
				OperationHelper.F(),
				"."
			}));
		}
	}
}
