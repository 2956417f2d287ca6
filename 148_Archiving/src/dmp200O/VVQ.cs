using System;
using System.IO;

using dmp200V;
using dmp200k;
using dmp200l;
using dmp200O;
using dmp200j;
using dmp200I;

namespace dmp200O
{
	/// <summary>
	/// Writes encoded data to a file.
	/// </summary>
	class VVQ : Ps
	{
		/// <exclude/>
		public VVQ()
		{
		}

		/// <exclude/>
		public String bx()
		{
			String desc = "<rsb:info desc='Write encoded data to a file.'>" +
				"<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>" +
				"<input name=force desc='If force is set to true, the operation will create" +
				" missing directories.' values='true,false' def='true'/>" +
				"<input name=file desc='The name of the file.'" +
				" required=true/>" +
				"<input name=data desc='The data to be written to the file.' required=true/>" +
				"<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" +
				"<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" +
				"<output name=file desc='The full path of the file written to.'/>" +
				"<output name=cdate desc='The modified date of the file.'/>" +
				"</rsb:info>";

			return desc;
		}


		/// <exclude/>
		public void bY(ILQ proc)
		{
			IQj fileService = (IQA)proc.fu("file.service");

			// Get required parameter:
			String path;
			try
			{
				path = VVd.v(proc.fJ(proc.fk("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new Cg("file:write", VVd.A(ex));
			}

			String realPath;
			try
			{
				realPath = fileService.RJ(path);
			}
			catch (System.IO.IOException fileE)
			{
				throw new Cg("file:write", VVd.A(fileE));
			}

			// Get optional parameters:

			// Mode: 
			// Mode options are: truncate, append.
			String _mode = proc.fk("mode");
			if (_mode == null)
			{
				_mode = "truncate";
			}
			bool shouldTruncate = false;
			if (_mode.Equals("truncate"))
			{
				shouldTruncate = true;	// true: Remove whole file and create fresh.
			}

			// A mode other than "truncate" or "append" sets neither flag, which gives plain "w"
			// with no truncation.
			bool shouldAppend = (_mode.Equals("append"));

			// Force:
			bool force = VeY.l(proc.fk("force"));

			// Data to be written:
			String inData = proc.fk("data");

			// Encoding of data.
			String inEnc = (proc.fk("encoding") ?? "UTF-8").ToUpper();

			// Create mode:
			// Use "w" for write.
			// Use "w+" for append.
			String sMode = "w";
			if (shouldAppend)
			{ 
				sMode += "+";
			}

			if (force)
			{ 
				sMode += "f";
			}

			// Check that the inputs are valid:
			if (realPath == null || realPath.Equals("") || realPath.Equals("."))
			{
				VVd.H("The file name specified \"" + realPath + "\" is not a valid file name.");
			}

			// Create the file and write contents:
			try
			{
                // Write out original character codes:
                byte[] binarr = System.Text.Encoding.GetEncoding(inEnc).GetBytes(inData);
				Iwr curFile = (Iwr)fileService.VC(path, sMode, shouldTruncate);

			    curFile.fg(binarr);

				// ka is not in a finally block, so if fg throws, the close is skipped.
				curFile.ka();
			}
			catch (System.IO.IOException fileE)
			{
				VVd.T(fileE,
					 "Unable to write data to \"" +
					path + "\". " +
					"Error: " + VVd.A(fileE) + ".");
			}

			// Set outputs:
			proc.iu("file", path);
			proc.iu("cdate", VVd.N());
			proc.im("File write.", "File \"" + path + "\" was created on " + VVd.N() + ".");
		}
	}
}
