/*
 * Writes the data input to a file as text in a chosen encoding, and reports the file path and
 * cdate as one output row. Execute decodes the path and checks the name that fS.am resolves from
 * it. It then builds an options string from mode and force, and writes the encoded bytes through
 * the stream that fS.E returns.
 */
namespace App.CertificateSelection
{
	using System;

	internal class WriteFile : ServiceOperation
	{

		public string GetDescriptor()
		{
			string result = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return result;
		}

		public void Execute(ExecutionContext context)
		{
			IFileServiceExtended fS = (FileServiceImpl)context.Ow("file.service");

			string fname;
			try
			{
				fname = OperationUtil.H(context.OJ(context.Of("file")),"utf-8");
			}
			catch (Exception ex)
			{
				throw new OperationException("file:write", OperationUtil.e(ex));
			}

			string realName;
			try
			{
				realName = fS.am(fname);
			}
			catch (System.IO.IOException ex)
			{
				throw new OperationException("file:write", OperationUtil.e(ex));
			}


			// Mode defaults to 'truncate'. The checks are exact, so 'Append' or any other value
			// sets neither truncate nor append and leaves options as plain 'w'.
			string mode = context.Of("mode");
			if (mode == null)
			{
				mode = "truncate";
			}
			bool truncate = false;
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}
			bool append = mode.Equals("append");

			bool force = BoolParser.F(context.Of("force"));
			string data = context.Of("data");
			string e = (context.Of("encoding") ?? "UTF-8").ToUpper();

			// Mode 'append' with force true gives 'w+f' and truncate false; the default mode with
			// force false gives 'w' and truncate true.
			string options = "w";
			if (append)
			{
				options += "+";
			}
			if (force)
			{
				options += "f";
			}
			// The validated name is the one resolved by am, while fname is what gets opened. Null,
			// empty and '.' are rejected.
			if (realName == null || realName.Equals("") || realName.Equals("."))
			{
				OperationUtil.C("The file name specified \"" + realName + "\" is not a valid file name.");
			}

			try
			{
				// Encoding.GetEncoding throws ArgumentException for an unknown name, and GetBytes
				// throws ArgumentNullException when data is null. Neither is an IOException, so
				// neither reaches the handler below.
				byte[] bytes = System.Text.Encoding.GetEncoding(e).GetBytes(data);
				FileStream fileStm = (FileStream)fS.E(fname,options, truncate);
				fileStm.OK(bytes);
				fileStm.aE();
			}
			catch (System.IO.IOException ex)
			{
				OperationUtil.F(ex, "Unable to write data to \"" + fname + "\". Error: " + OperationUtil.e(ex) + ".");
			}

			context.PL("file",fname);
			context.PL("cdate",OperationUtil.H());
			context.Py("File write.","File \"" + fname + "\" was created on " + OperationUtil.H() + ".");
		}
	}

}
