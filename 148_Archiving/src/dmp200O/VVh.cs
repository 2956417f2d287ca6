using System;
using System.IO;

using dmp200V;
using dmp200j;
using dmp200k;
using dmp200I;

namespace dmp200O
{
	/// <summary>
	/// Creates the directory specified by the path.
	/// </summary>
	class VVh : Ps
	{
		/// <exclude/>
		public VVh()
		{
		}

		/// <exclude/>
		public String bx()
		{
			String desc = "<rsb:info desc='Creates the directory specified by the path.'>" +
				"<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>" +
				"<input name=force desc='If force is set to true, the operation will create" +
				" missing directories.' values='true,false' def='true'/>" +
				"<input name=path desc='The path of the directory to be" +
				" created.' required=true/>" +
				"<output name=path desc='The directory created.'/>" +
				"<output name=cdate desc='The create date of the directory.'/>" +
				"</rsb:info>";

			return desc;
		}

		/// <exclude/>
		public void bY(ILQ proc)
		{
			// Get the file service:
			IQY fileService = (IQA)proc.fu("file.service");

			// Get the path of the directory to be created:
			// Get required input parameters:
			String path;
			try
			{
				path = VVd.v(proc.fJ(proc.fk("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new Cg("file:MakeDir", VVd.A(ex));
			}

			// Get optional parameters:
			String mode = "";

			// Force?
			bool force = VeY.l(proc.fk("force"));
			if (force)
			{
				mode += "f";
			}


			// Check that the path is valid:
			if (path == null || path.Equals(""))
			{
				VVd.H("Directory could not be created because invalid path was specified.");
			}

			// Create the directory:
			try
			{
				fileService.ii(path, mode);
			}
			catch (System.IO.IOException fileE)
			{
				String emsg = VVd.A(fileE);
				VVd.H("Unable to create directory to \"" +
					path + "\". " +
					"Error: " + emsg + ".");
			}

			// Set outputs:
			proc.iu("path", path);
			// VVd.N is called again for the message, so the two times may differ slightly.
			proc.iu("cdate", VVd.N());
			proc.im("Directory creation.", "Directory \"" + path + "\" was created on " + VVd.N() + ".");
		}
	}
}
