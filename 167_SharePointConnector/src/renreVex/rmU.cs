/*
 * Reads a text file through the context's file service and pushes one output row per record,
 * numbered from 1. Newline separators go through TextReader.ReadLine; any other separator is found
 * by scanning a buffer that grows as text is read. The stream is closed in finally, and any
 * failure while closing is ignored.
 */
using rsswrap200b;
using rsswrap200t1;
using rsb200;

namespace renreVex {
	class rmU : ob {


		public string tV() {
			string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></rsb:info>";
			return info;
		}

		public void Ln(pQU context) {
			pbw fileService = (pbn)context.io("file.service");
			string path;
			try {
				path = rmH.G(context.ip(context.iB("file")),"utf-8");
			}
			catch (System.Exception ex) {
				throw new Ym("file:readLine", rmH.AY(ex));
			}
			string fullPath;
			pQs stream = null;
			try {
				string separator = bw.Yv(context.iB("separator"), (string)"\n");
				fullPath = fileService.jp(path);
				stream = (pQs)fileService.Mz(path, "r", false);
				int lineNumber = 1;
				System.IO.TextReader reader = pKH.I(stream, (context.iB("encoding") ?? "UTF-8").ToUpper());
				// \n, \r and \r\n all take the ReadLine path, which splits on any of the three
				// line endings, whichever one was chosen.
				if(bw.YF("\n", separator) || bw.YF("\r", separator) || bw.YF("\r\n", separator)) {
					string line;
					while((line = reader.ReadLine()) != null) {
						EmitRow(context, line, lineNumber, fullPath);
						lineNumber++;
					}
				}
				else {
					pmV buffer = new pmV();
					char[] chunk = new char[204800];
					int read;
					// Reads up to 204800 chars per pass; a separator split across two reads is
					// still found, because unmatched text stays in the buffer.
					while((read = reader.Read(chunk, 0, chunk.Length)) > 0) {
						buffer.uB(chunk, 0, read);
						int index = 0;
						int start = 0;
						while((index = buffer.I(separator, index)) >= 0) {
							EmitRow(context, pmC.k(buffer, start, index), lineNumber, fullPath);
							index += separator.Length;
							start = index;
							lineNumber++;
						}
						if(start > 0) {
							buffer = new pmV(pmC.k(buffer, start));
						}
					}
					// Whatever follows the last separator is emitted as a final row, even when it
					// is empty, as for a file ending in the separator.
					EmitRow(context, buffer.ToString(), lineNumber, fullPath);
				}
			}
			catch (System.IO.IOException ex) {
				throw new Ym("file:read", rmH.AY(ex));
			}
			finally {
				try {
					if(stream != null) {
						stream.FA();
					}
				}
				catch (System.Exception) {
				}
			}
		}

		private static void EmitRow(pQU context, string data, int lineNumber, string fullPath) {
			context.Kc("data", data);
			context.Kc("line", string.Concat(lineNumber));
			context.Kp("File read.", "File data for "+fullPath);
		}
	}
}
