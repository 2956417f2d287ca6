/*
 * The make-directory operation checks the converted path, calls ss on the file service with 'f'
 * when force is true, and reports the path and a cdate value from WFC.N() as outputs.
 */
namespace ruo200u
{
	internal class WFj : dg
	{
		public string Ug()
		{
			string json = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return json;
		}

		public void UU(Fia context)
		{
			FbW iFileService = (FbY)context.fg("file.service");
			string path;
			try
			{
				path = WFC.K(context.fJ(context.fo("path")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new Ev("file:MakeDir", WFC.M(ex));
			}
			string options = "";
			if (Wnv.D(context.fo("force")))
			{
				options += "f";
			}
			// A null or empty path is caught here, before ss is reached.
			if (path == null || path.Equals(""))
			{
				WFC.H("Directory could not be created because invalid path was specified.");
			}
			try
			{
				iFileService.ss(path, options);
			}
			catch (System.IO.IOException ex)
			{
				// Unlike the other operations, an IOException here goes to WFC.H with a message
				// and is not wrapped in an Ev.
				WFC.H("Unable to create directory to \"" + path + "\". Error: " + WFC.M(ex) + ".");
			}
			// Outputs are set after the ss call.
			context.sr("path", path);
			context.sr("cdate", WFC.N());
			context.sm("Directory creation.", "Directory \"" + path + "\" was created on " + WFC.N() + ".");
		}

		public WFj()
		{
		}
	}
}
