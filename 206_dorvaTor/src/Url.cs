/*
 * Returns the file name, with its extension, from the path in the attribute value.
 */
namespace dorvaTor 
{
internal class Url : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The name of the file including the file extension.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		// An empty string is returned when either Uni.MB or Uni.MJ holds for the value. Otherwise
		// "dir/c.txt" gives "c.txt".
		if (Uni.MB(value) || Uni.MJ(value)) {
			return "";
		} else {
			return System.IO.Path.GetFileName(value);
		}
	}
}
}
