/*
 * Returns the extension of the path in the attribute value, including its leading dot.
 */
namespace dorvaTor 
{
internal class UrW : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		if (Uni.MB(value)) {
			return "";
		} else {
			// Path.GetExtension keeps only the last extension: "a.tar.gz" gives ".gz", and a name
			// without an extension gives "".
			return System.IO.Path.GetExtension(value);
		}
	}
}
}
