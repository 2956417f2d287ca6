/*
 * Returns the CreationTime of a path in the attribute value, formatted by Ca with "s", or an empty
 * string.
 */
namespace dorvaTor 
{
internal class Urx : Unr, Al {
	

	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The creation time of a file.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		// The same existence test as UrV applies: the path must exist as a file or as a directory,
		// or "" is returned.
		if (Uni.MB(value) || !(System.IO.File.Exists(value) || System.IO.Directory.Exists(value))) {
			return "";
		} else {
			Ung date;
			System.IO.FileInfo fi = new System.IO.FileInfo(value); 
			date = new Ung(fi.CreationTime);
			return date.Ca("s");
		}
	}
}
}
