using System;
using System.IO;

using dmp200V;
using dmp200l;
using dmp200k;
using dmp200O;
using dmp200I;

namespace dmp200O
{
	/**
	 * Reads a text file and pushes the data out.
	 */
	class VVN : Ps
	{
		/** @exclude */
		public VVN()
		{
		}

		/** @exclude */
		public String bx()
		{
			String desc = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
				"<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>" +
				"<input name=file desc='The name of the file to read.' required=true/>" +
				"<input name=encoding desc='The encoding of the file.' default='UTF-8' />" +
				"<output name=data desc='The file data.'/>" +
				"</rsb:info>";

			return desc;
		}

		/** @exclude */
		public void bY(ILQ proc)
		{
			IQj fileService = (IQA)proc.fu("file.service");

			String path;
			try
			{
				path = VVd.v(proc.fJ(proc.fk("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new Cg("file:read", VVd.A(ex));
			}

			String outFileName;
			try
			{
				// RJ is only used for the message text; reading still uses the unresolved path.
				outFileName = fileService.RJ(path);

				// If no encoding input is given, fk may return null and UTF-8 is then used.
				proc.iu("data", IQO.F(proc, path, (proc.fk("encoding") ?? "UTF-8").ToUpper()));
			}
			catch (System.IO.IOException fileE)
			{
				throw new Cg("file:read", VVd.A(fileE));
			}

			proc.im("File read.", "File data for " + outFileName);
		}
	}
}
