/*
 * Writes text to a file whose path is given at construction, creating the file at that point if
 * file.b() is false. tN does nothing for an empty path or empty text and wraps any failure in WWf.
 */
using System;

using System.IO;


using  rxo220u;

namespace rxo220u
{
	internal class WWI : WcA {
		private string path;
		public void tN(string text) {
			if (path == null || path.Length <= 0)
				return ;
			if (text == null || text.Length <= 0)
				return ;
			cuB file = new cuB(path);
			try {
				ckp writer = new ckp(file, true);
				writer.kv(pO.FE(text));
				writer.Jt();
			} catch (Exception ex) {
				throw new WWf(ex);
			}
		}
		public WWI(string fileName) {
			path = fileName;
			cuB file = new cuB(path);
			if (!file.b()) {
				try {
					file.K();
				} catch (IOException ex) {
					throw new WWf(ex);
				}
			}
		}
	}
}
