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
	 * Reads a text file and pushes its lines out.
	 */
	class VVe : Ps
	{
		/** @exclude */
		public VVe()
		{
		}

		/** @exclude */
		public String bx()
		{
			String desc = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
				"<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>" +
				"<input name=file desc='The name of the file to read.' required=true/>" +
				"<input name=separator desc='The separator of the file'" +
				" default='\n' />" +
				"<input name=encoding desc='The encoding of the file.' default='UTF-8' />" +
				"<output name=line desc='The line number of the file.'/>" +
				"<output name=data desc='The file data.'/>" +
				"</rsb:info>";

			return desc;
		}

		/**
		 * Execute the procedure.
		 */
		/** @exclude */
		public void bY(ILQ proc)
		{
			IQY fileService = (IQA)proc.fu("file.service");


			String path;
			try
			{
				path = VVd.v(proc.fJ(proc.fk("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new Cg("file:readLine", VVd.A(ex));
			}

			String realPath;
			Iwr curFile = null;
			try
			{
				// The separator defaults to "\n"; any of "\n", "\r" or "\r\n" selects ReadLine,
				// which splits on all three.
				String separator = NU.kT(proc.fk("separator"), "\n");

				realPath = fileService.RJ(path);
				curFile = (Iwr)fileService.VV(path, "r", false);
				int lineCount = 1;
				System.IO.TextReader r = IQO.Z(curFile, (proc.fk("encoding") ?? "UTF-8").ToUpper());
				if (NU.kA("\n", separator) || NU.kA("\r", separator) || NU.kA("\r\n", separator))
				{
					String line;
					while ((line = r.ReadLine()) != null)
					{
						outputLine(proc, line, lineCount, realPath);
						lineCount++;
					}
				}
				else
				{
					// Custom separator.
					IPL sb = new IPL();

					// The text is read in chunks of 204800 chars, and a separator split across two
					// chunks is found once the second chunk is appended.
					char[] carr = new char[200 * 1024];
					int nread;

					while ((nread = r.Read(carr, 0, carr.Length)) > 0)
					{
						sb.Vu(carr, 0, nread);

						int bufOffset = 0;	// Must initialize to 0
						int num;	// will be the index of the first separator in the buffer
						while ((num = sb.r(separator, bufOffset)) >= 0)
						{
							outputLine(proc, IPN.O(sb,bufOffset,num), lineCount, realPath);
							// Searching resumes after the separator, so for "a;b;" with ";" the
							// lines are "a" and "b" and "" is left over.
							bufOffset = num + separator.Length;
							lineCount++;
						}

						if (bufOffset > 0)
						{
							// delete characters already returned in the data
							// this will not have to re-copy **every** single character for each line.
							sb = new IPL(IPN.D(sb,bufOffset));
						}
					}

					// Flush any remaining data out
					outputLine(proc, sb.ToString(), lineCount, realPath);
				}
			}
			catch(System.IO.IOException fileE)
			{
				throw new Cg("file:read", VVd.A(fileE));
			}
			finally
			{
				try
				{
					if (curFile != null)
					{
						curFile.ka();
					}
				}
				catch (Exception)
				{
					// Ignore errors on close.
				}
			}
		}

		private static void outputLine(ILQ proc, String data, int lineCount, String realfilename)
		{
			proc.iu("data", data);
			proc.iu("line",""+lineCount);
			proc.im("File read.", "File data for " + realfilename);
		}
	}
}
