/*
 * Returns the LastWriteTime of a path in the attribute value, formatted by Ca with "s", or an
 * empty string.
 */
namespace dorvaTor 
{
internal class UrV : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The last modification time of a file.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		// A path is accepted if it exists as either a file or a directory. Anything else,
		// including a value the Uni.MB check rejects, yields "".
		if (Uni.MB(value) || !(System.IO.File.Exists(value) || System.IO.Directory.Exists(value))) {
			return "";
		} else {
			Ung date;
			System.IO.FileInfo fi = new System.IO.FileInfo(value); 
			date = new Ung(fi.LastWriteTime);
			return date.Ca("s");
		}
	}
}
}
