/*
 * Opens a file for writing via FileTarget.X and stores the result in the inherited akc field;
 * every constructor chains to the last one.
 */
namespace App.Labels {
	internal sealed class FileWriter2 : StreamBase {

		internal FileWriter2(FileTarget target) : this(target.m(), false) {}

		internal FileWriter2(string b) : this(b, false) {}

		internal FileWriter2(string b, bool toAppend) : this(b, toAppend, System.IO.FileShare.None) {}

		internal FileWriter2(string fileName, bool toAppend, System.IO.FileShare share) {
			try {
				base.akc = FileTarget.X(fileName, toAppend ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			} catch (System.Exception e) {
				// Any failure comes out as an IOException, with the original exception kept as its
				// inner exception.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
